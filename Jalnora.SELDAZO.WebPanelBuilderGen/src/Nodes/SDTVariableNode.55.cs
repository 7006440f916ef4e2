/*
 * Supplies default property values for a designer node bound to a field of a structured data type
 * (SDT) in a web panel design. GetDefaultValue switches on the property name. Some defaults are
 * read from other entries in the supplied property bag, some from the node's place in the tree,
 * and some from the web pattern's settings or generator. SDT fields are found by resolving the SDT
 * reference and looking up the FieldSpecifier path. PropertyToSDTITem and IsImageVariable decide
 * whether an alternate text default applies.
 */
#region Imports

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Extensions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Web;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using System;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Edits;
using System.Linq;
using Artech.Common.Properties;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node and the controls and variables it owns. Each name template embeds the
    // {InternalName} placeholder, so two nodes of this type get distinct control and variable
    // names.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]

    [ControlDef(
    "Variable",
    ControlType_Enum.ClientControl,
    ControlVisibilityType_Enum.Always,
    "SDTVar_{InternalName}",
    true
    )]

    [ControlDef(
    "RequiredTextBlock",
    ControlType_Enum.ClientControl,
    ControlVisibilityType_Enum.Always,
    "TextBlock_var_Required_{InternalName}",
    true
    )]

    [ControlDef(
    "Label",
    ControlType_Enum.ClientControl,
    ControlVisibilityType_Enum.Always,
    "TextBlock_var_{InternalName}",
    true
    )]

    [ControlDef(
    "LeftText",
    ControlType_Enum.ClientControl,
    ControlVisibilityType_Enum.Always,
    "{InternalName}_var_LeftText",
    true
    )]

    [ControlDef(
    "RightText",
    ControlType_Enum.ClientControl,
    ControlVisibilityType_Enum.Always,
    "{InternalName}_var_RightText",
    true
    )]

    [ControlDef(
    "ContextHelpImage",
    ControlType_Enum.ClientControl,
    ControlVisibilityType_Enum.Always,
    "{InternalName}_var_ContextHelpImage",
    true
    )]

    [ControlDef(
    "TableContainer",
    ControlType_Enum.ClientControl,
    ControlVisibilityType_Enum.Always,
    "Table_Container_{InternalName}",
    true
    )]

    [ControlDef(
    "RunTimeSelectorTextBlock",
    ControlType_Enum.ClientControl,
    ControlVisibilityType_Enum.Always,
    "RunTimeSelector_TextBlock_{InternalName}",
    true
    )]

    [ControlDef(
    "ColumnsFilterSection",
    ControlType_Enum.ClientControl,
    ControlVisibilityType_Enum.Always,
    "{InternalName}_ColumnsFilterSection",
    true
    )]

    [VariableDef(
    "SelectionSummaryVariable",
    VariableVisibilityType_Enum.Always,
    "SelectionSummary_{InternalName}",
    true)]

    [VariableDef(
    "RowSelectionVariable",
    VariableVisibilityType_Enum.Always,
    "S_{InternalName}",
    true)]

    [VariableDef(
    "IsVisibleSDTVariable",
    VariableVisibilityType_Enum.Always,
    "IsVisibleSDTVar_{InternalName}",
    true)]

    [VariableDef(
    "GridKeySDT",
    VariableVisibilityType_Enum.Always,
    "GridKey_{InternalName}",
    true)]

    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // Returns true when value holds a usable default and false when none applies. Every named
        // case assigns value before returning, and unlisted names throw instead.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            SDT SDT;
            SDTItem SDTitem;
            WebPanelDesignerSettings settings;
            string SDTLevel;
            BasedOnReference basedOn;
            switch (propertyName)
            {
                case "Description":
                    // Starts from an empty string, so a missing SDT or field specifier falls
                    // through to a false result.
                    value = "";
                    SDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
                    if (SDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                    {
                        // SDT.Get can throw on a specifier that no longer matches the structure.
                        // The catch turns that into "no default" rather than letting the designer
                        // fail.
                        try
                        {
                            SDTitem = (SDTItem)SDT.Get(properties.GetPropertyValue<string>("FieldSpecifier"));
                            if (SDTitem != null)
                            {
                                value = SDTitem.Description;
                            }
                        }
                        catch (System.Exception)
                        {
                            value = null;
                            return false;
                        }
                    }
                    // Only a non-empty description counts; an item whose description is "" still
                    // returns false.
                    return !Util.StringIsNullOrEmpty((string)value);
                case "FieldSpecifier":
                    // Prefixes the field with the level path of the enclosing SDT node, e.g. level
                    // "Items" and Field "Price" give "Items.Price", while an empty level gives
                    // just "Price". With a non-empty level the concatenation is never null, so
                    // this case then always returns true.
                    GetParentSDTAndLevel(this, out SDTLevel);
                    if (Util.StringIsNullOrEmpty(SDTLevel))
                    {
                        value = properties.GetPropertyValue<string>("Field");
                    }
                    else
                    {
                        value = SDTLevel + "." + properties.GetPropertyValue<string>("Field");
                    }
                    return value != null;
                case "SDT":
                    // The SDT default is the parent's SDT reference; the level output is not used
                    // here.
                    value = GetParentSDTAndLevel(this, out SDTLevel);
                    return value != null;
                case "Height":
                case "Width":
                    basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    // Columns inside a grid, and nodes with no BasedOn reference, get an empty
                    // size instead of inheriting one.
                    if (basedOn == null || Parent is GridColumnsNode)
                    {
                        value = "";
                        return true;
                    }
                    KBObject basedOnItem = Model.Objects.Get(basedOn.Key);
                    // Copies GxWidth or GxHeight from the based-on object, matching the requested
                    // dimension.
                    value = basedOnItem.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                    return true;
                case "DescriptionTheme":
                    value = GetDefaultDescriptionThemeValue();
                    return true;
                case "Readonly":
                    value = true;
                    return true;
                case "LeftTextTheme":
                    // The side text class depends on the web form generator of the enclosing
                    // pattern: one class for DotNetWebForms, "SideLabel" otherwise. RightTextTheme
                    // below follows the same rule.
                    if (((WebFormNode)GetWebPattern()).GetWebFormGenerator() == WebFormGenerators_Enum.DotNetWebForms)
                    {
                        value = new ClassType(Model, "TextBlock_LeftText");
                        return value != null;
                    }
                    value = new ClassType(Model, "SideLabel");
                    return value != null;
                case "RightTextTheme":
                    if (((WebFormNode)GetWebPattern()).GetWebFormGenerator() == WebFormGenerators_Enum.DotNetWebForms)
                    {
                        value = new ClassType(Model, "TextBlock_RightText");
                        return value != null;
                    }
                    value = new ClassType(Model, "SideLabel");
                    return value != null;
                case "Theme":
                    // Compares the exact runtime type, so subclasses of GridColumnsNode do not
                    // take this branch, unlike the `is` tests used elsewhere.
                    if (Parent.GetType() == typeof(GridColumnsNode))
                    {
                        SDTitem = (SDTItem)GetSDTFromReference(this.SDT).Get(this.FieldSpecifier);
                        // Image fields in a grid column get a dedicated image class; every other
                        // field type gets the plain grid class.
                        if (SDTitem != null && SDTitem.Type == eDBType.IMAGE)
                        {
                            value = new ClassType(Model, "Attribute_Image_Grid");
                            return true;
                        }
                        value = new ClassType(Model, "Attribute_Grid");
                        return true;
                    }
                    AttributesNode attributesNode = GetParent<AttributesNode>();
                    // Fields in an attributes section that sits under a grid or a multiple
                    // selection node use the box class.
                    if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                    {
                        value = new ClassType(Model, "Attribute_Box");
                        return true;
                    }
                    // Outside grids, the helper picks among the transaction classes passed here;
                    // the choice is made inside GetDefaultThemeForItem.
                    value = GetDefaultThemeForItem(Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
                    return true;
                case "ShowInExtraSmall":
                    // Only the first child of the parent is shown on extra small screens by
                    // default.
                    value = (Parent.Nodes.First() == this);
                    return true;
                case "ShowInSmall":
                    // Defaults cascade downward: Small follows Medium, which in turn follows
                    // Large, so setting Large alone carries through the smaller sizes.
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "RequiredSymbol":
                    // The required symbol and its class come from the web panel designer settings
                    // of the pattern; a null setting means no default.
                    settings = WebPattern.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.RequiredSymbol;
                    return value != null;
                case "AlternateText":
                    value = null;
                    // Alternate text defaults to the description only when the field's BasedOn is
                    // an image attribute or domain; otherwise value stays null and false is
                    // returned.
                    SDTitem = PropertyToSDTITem(properties);
                    if (SDTitem != null && IsImageVariable(SDTitem.BasedOn, Model))
                    {
                        value = properties.GetPropertyValue<string>("Description");
                    }
                    return value != null;
                case "RequiredSymbolTheme":
                    settings = WebPattern.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.RequiredSymbolClass;
                    return value != null;
                case "AutoResize":
                    // AutoResize mirrors the based-on attribute's own setting and is true when
                    // there is no BasedOn.
                    basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (basedOn != null)
                    {
                        KBObject attribute = Model.Objects.Get(basedOn.Key);
                        value = attribute.GetPropertyValue<bool>("AutoResize");
                        return true;
                    }
                    value = true;
                    return true;
                default:
                    // Any property not handled above is a definition error and is reported with
                    // the property and node names.
                    throw new WebPanelDesignerException(string.Format(Messages.PropertyDefaultValueNotDefined, propertyName, Name));
            }
        }

        // Resolves the SDT item named by the bag's SDT and FieldSpecifier values, returning null
        // when either is missing. Unlike the Description case, an exception from SDT.Get is not
        // caught here.
        private SDTItem PropertyToSDTITem(IPropertyBag properties)
        {
            SDT SDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
            if (SDT == null)
            {
                return null;
            }

            if (properties.GetPropertyValue<string>("FieldSpecifier") != null)
            {
                return (SDTItem)SDT.Get(properties.GetPropertyValue<string>("FieldSpecifier"));
            }
            return null;
        }


        // Returns true only when the referenced object is an attribute or a domain of IMAGE type;
        // a null reference or any other object kind yields false.
        private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef == null) return false;
            KBObject basedOn = model.Objects.Get(basedOnRef.Key);
            if (basedOn is Jalnora.Genexus.Common.Objects.Attribute && (basedOn as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.IMAGE) return true;
            if (basedOn is Domain && (basedOn as Domain).Type == eDBType.IMAGE) return true;
            return false;
        }
    }
}
