/*
 * Supplies default property values for a designer node bound to a field of an SDT variable, and
 * resolves that field's definition. GetDefaultValue switches on the property name and builds a
 * value from the property bag, the referenced knowledge-base object, the designer settings or the
 * node's place in the tree. Its return value says whether a usable default was produced, and any
 * unhandled name throws. PropertyToSDTITem and IsImageVariable serve the AlternateText case.
 * Several defaults read other properties, such as Field, FieldSpecifier or ShowInLarge, so their
 * results depend on those values.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Attributes;
using Artech.Core.UI.Controls.EditDescription;
using Artech.Core.UI.Controls.EditDescription.PropertyEditors;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.EventHandlers;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Expressions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesignerCommonControls;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties.PropertyEditors;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Properties.PropertyEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using BasedOnReference = Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every control and variable name pattern below embeds the {InternalName} placeholder.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Behind, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Behind, "{InternalName}_var_LeftText", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Behind, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Behind, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Behind, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Behind, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Behind, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Behind, "{InternalName}_var_ContextHelpImage", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Behind, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Behind, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Behind, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Behind, "S_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
                                   INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // Returns true when value holds a default for propertyName and false when none could be
        // produced, for example when a settings value or the field name is null. Names with no
        // case fall through to the exception at the end.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Height":
                case "Width":
                    BasedOnReference reference = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    // Nodes with no BasedOn reference, and nodes placed inside a grid's columns,
                    // get an empty size. It is still reported as found.
                    if (reference == null || Parent is GridColumnsNode)
                    {
                        value = "";
                        return true;
                    }
                    // The property name is mapped to the KB object's own property: "Width" reads
                    // "GxWidth" and any other name reaching here, that is "Height", reads
                    // "GxHeight".
                    KBObject basedOnObject = MetadataAccessHelper.GetKBObject(Model, reference.KBObject);
                    value = basedOnObject.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                    return true;
                case "RequiredSymbol":
                    WebPanelDesignerSettings settingRequired = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settingRequired.RequiredSymbol;
                    // Reports no default when the designer settings have no required symbol
                    // configured.
                    return value != null;
                case "RequiredSymbolTheme":
                    WebPanelDesignerSettings settingTheme = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settingTheme.RequiredSymbolTheme;
                    return value != null;
                case "LeftTextTheme":
                    WebFormNode webFormNode = FormDesignerPart.RootNode as WebFormNode;
                    // Any generator other than WebForm picks the "TextBlock_LeftText" class, and
                    // WebForm picks "SideLabel". Because a new ClassType is always assigned, this
                    // case returns true.
                    if (webFormNode.Generator != WebFormGenerators_Enum.WebForm)
                    {
                        value = new ClassType(Model, "TextBlock_LeftText");
                    }
                    else
                    {
                        value = new ClassType(Model, "SideLabel");
                    }
                    return value != null;
                case "RightTextTheme":
                    webFormNode = FormDesignerPart.RootNode as WebFormNode;
                    if (webFormNode.Generator != WebFormGenerators_Enum.WebForm)
                    {
                        value = new ClassType(Model, "TextBlock_RightText");
                    }
                    else
                    {
                        value = new ClassType(Model, "SideLabel");
                    }
                    return value != null;
                case "DescriptionTheme":
                    value = GetDefaultDescriptionThemeValue();
                    return true;
                case "FieldSpecifier":
                    string FieldInSDT = string.Empty;
                    // The out value is the path of the enclosing SDT field, if any. The returned
                    // reference is ignored here and used by the "SDT" case.
                    GetParentSDTAndLevel(this, out FieldInSDT);
                    if (!string.IsNullOrEmpty(FieldInSDT))
                    {
                        // Qualifies the field with its parent path, e.g. a parent path "Items" and
                        // Field "Price" give "Items.Price". Concatenation never yields null, so
                        // this branch always returns true.
                        value = FieldInSDT + "." + properties.GetPropertyValue<string>("Field");
                        return value != null;
                    }
                    else
                    {
                        // At top level the specifier is just the field name. The result is false
                        // only when Field is null.
                        value = properties.GetPropertyValue<string>("Field");
                        return value != null;
                    }
                case "Description":
                    value = "";
                    // The description is the name of the SDT item found through FieldSpecifier. If
                    // the SDT or specifier is missing, value stays "" and the method returns
                    // false.
                    Jalnora.Genexus.Common.Objects.SDT fieldSDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
                    if ((fieldSDT != null) && (properties.GetPropertyValue<string>("FieldSpecifier") != null))
                    {
                        try
                        {
                            var sdtRef = (SDTItem)fieldSDT.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
                            if (sdtRef != null)
                            {
                                value = sdtRef.Name;
                            }
                        }
                        catch (System.Exception)
                        {
                            // Any failure while looking up or casting the item is reported as "no
                            // default" instead of propagating.
                            value = null;
                            return false;
                        }
                    }
                    return !string.IsNullOrEmpty((string)value);
                case "SDT":
                    // Reuses FieldInSDT only as the required out argument. The default is the SDT
                    // reference found for this node.
                    value = GetParentSDTAndLevel(this, out FieldInSDT);
                    return value != null;
                case "Readonly":
                    value = true;
                    return true;
                case "ShowInSmall":
                    // ShowInSmall copies ShowInMedium, which in turn defaults to ShowInLarge, so
                    // an unset chain inherits from the large size.
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "ShowInExtraSmall":
                    // By default only the first child of the parent node is shown at the
                    // extra-small size.
                    value = Parent.Children.First() == this;
                    return true;
                case "AlternateText":
                    value = null;
                    // Alternate text defaults to the description only for fields based on an image
                    // attribute or domain. Otherwise value stays null and false is returned.
                    SDTItem alternateItem = PropertyToSDTITem(properties);
                    if (alternateItem != null && IsImageVariable(alternateItem.BasedOn, Model))
                    {
                        value = properties.GetPropertyValue<string>("Description");
                    }
                    return value != null;
                case "AutoResize":
                    // Without a BasedOn reference AutoResize defaults to true. Otherwise it copies
                    // the referenced KB object's own AutoResize value.
                    BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (basedOn != null)
                    {
                        KBObject objBasedOn = MetadataAccessHelper.GetKBObject(Model, basedOn.KBObject);
                        value = objBasedOn.GetPropertyValue<bool>("AutoResize");
                    }
                    else
                    {
                        value = true;
                    }
                    return true;
                case "Theme":
                    // The exact type is compared, so a node whose parent is a subclass of
                    // GridColumnsNode does not take this branch, unlike the `is` test in the size
                    // cases.
                    if (Parent.GetType() == typeof(GridColumnsNode))
                    {
                        // Grid columns holding an image-typed SDT item get "Attribute_Image_Grid".
                        // All other grid columns get "Attribute_Grid".
                        SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetItem(FieldSpecifier);
                        if (sdtItem != null && sdtItem.Type == eDBType.IMAGE)
                        {
                            value = new ClassType(Model, "Attribute_Image_Grid");
                        }
                        else
                        {
                            value = new ClassType(Model, "Attribute_Grid");
                        }
                        return true;
                    }
                    AttributesNode attributesNode = GetParent<AttributesNode>();
                    // Looks up the nearest AttributesNode ancestor. When its first child is a grid
                    // or multiple-selection node, the field gets "Attribute_Box".
                    if (attributesNode != null && (attributesNode.FirstChild is BaseGridNode || attributesNode.FirstChild is MultipleSelectionNode))
                    {
                        value = new ClassType(Model, "Attribute_Box");
                    }
                    else
                    {
                        // Otherwise the class comes from GetDefaultThemeForItem, given one
                        // candidate class name for each of its four alternatives.
                        value = GetDefaultThemeForItem(Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
                    }
                    return true;
                default: break;
            }
            // Reached only through the default branch. The message names the unknown property and
            // the node's expanded name.
            throw new WebPanelDesignerException(string.Format(ResHelper.GetString("GetDefaultPropertyException"), propertyName, GetExpandedName()));
        }

        // Resolves the SDT item selected by this node's SDT reference and FieldSpecifier. Returns
        // null when either is missing. Unlike the Description case, exceptions from the lookup or
        // cast are not caught here.
        private SDTItem PropertyToSDTITem(IPropertyBag properties)
        {
            Jalnora.Genexus.Common.Objects.SDT fieldSDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
            if ((fieldSDT != null) && (properties.GetPropertyValue<string>("FieldSpecifier") != null))
            {
                return (SDTItem)fieldSDT.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
            }
            return null;
        }

        // Decides whether a BasedOn reference points at image data. A null reference gives false.
        private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef == null)
            {
                return false;
            }
            // If the model returns no object, neither type test matches and the method returns
            // false.
            KBObject obj = model.Get(basedOnRef.KBObject);
            // Only an attribute or a domain whose DBType is IMAGE counts. Any other object type,
            // or another DBType, gives false.
            if (((obj is Jalnora.Genexus.Common.Objects.Attribute) && ((((Jalnora.Genexus.Common.Objects.Attribute)obj).DBType == eDBType.IMAGE))) ||
                ((obj is Domain) && (((Domain)obj).DBType == eDBType.IMAGE)))
            {
                return true;
            }
            return false;
        }
    }
}
