/*
 * Supplies default property values for an SDT-variable node in the web form designer tree.
 * GetDefaultValue switches on the property name and derives each default from one of three
 * sources: where the node sits among its parents, the SDT item that its SDT and FieldSpecifier
 * properties resolve to, or the form's designer and database settings. PropertyToSDTITem and
 * IsImageVariable do the SDT item lookup and the image-type test that the AlternateText default
 * relies on. A property name with no case here is an error and throws, not a missing default.
 */
using System;
using System.Linq;
using System.CodeDom;
using System.Windows.Forms;

using SELDAZO.Packages.Editors.UI;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Framework.IO;
using Artech.Common.Framework.Selection;
using Artech.Core.UI.Framework;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DataStores;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.ObjectDesignerProperties;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UI.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UI.WebHelpers;
using Jalnora.SELDAZO.ObjectDesigner.UI.Visual;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using Jalnora.SELDAZO.WebPanelBuilderGen.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The control and variable definitions name each generated element with a pattern containing
    // the {InternalName} placeholder, so every element name is tied to this node's internal name.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "SDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Always, "IsVisibleSDTVar_{InternalName}", true)]
    // Grid
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn
    {
        // Returns true when value holds a usable default and false when there is none. Every
        // branch assigns value before returning, so the out parameter is always set.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            switch (propertyName)
            {
                case "Theme":
                    {
                        // The exact type comparison means a subclass of GridColumnsNode does not
                        // take this branch and falls through to the AttributesNode checks below.
                        if (this.GetParent().GetType() == typeof(GridColumnsNode))
                        {
                            SDTItem gridSdtItem = null;
                            // This branch reads the node's own SDT and FieldSpecifier properties,
                            // while the other SDT lookups in this method read them from the
                            // property bag.
                            SDT gridSdt = this.GetSDTFromReference(SDT);
                            if (gridSdt != null && FieldSpecifier != null)
                            {
                                // Any exception from resolving the field path is treated as no
                                // matching item, so the theme falls back to Attribute_Grid and is
                                // not left unset.
                                try
                                {
                                    gridSdtItem = (SDTItem)gridSdt.GetFromHierarchy(FieldSpecifier);
                                }
                                catch (System.Exception)
                                {
                                    gridSdtItem = null;
                                }
                            }
                            // Inside grid columns a BITMAP item gets the image grid class, and
                            // every other item type gets Attribute_Grid.
                            if (gridSdtItem != null && gridSdtItem.Type == Jalnora.Genexus.Common.eDBType.BITMAP)
                            {
                                value = new ClassType(this.WebFormNode().Model, "Attribute_Image_Grid");
                                return true;
                            }
                            value = new ClassType(this.WebFormNode().Model, "Attribute_Grid");
                            return true;
                        }
                        // An attributes container directly under a grid or under a multiple
                        // selection gets Attribute_Box. In any other position, four candidate
                        // class names are passed to GetDefaultThemeForItem to choose from.
                        AttributesNode parentAttributes = this.GetParent<AttributesNode>();
                        if (parentAttributes != null && parentAttributes.GetParent() is BaseGridNode)
                        {
                            value = new ClassType(this.WebFormNode().Model, "Attribute_Box");
                            return true;
                        }
                        else if (parentAttributes != null && parentAttributes.GetParent() is MultipleSelectionNode)
                        {
                            value = new ClassType(this.WebFormNode().Model, "Attribute_Box");
                            return true;
                        }
                        else
                        {
                            value = GetDefaultThemeForItem(base.WebFormNode().Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
                            return true;
                        }
                    }
                case "LeftTextTheme":
                    // Web panel forms use SideLabel for both the left and right text, while other
                    // generators get a class specific to each side.
                    if ((this.WebFormNode().RootNode as WebFormNode).Generator == WebFormGenerators_Enum.WebPanel)
                    {
                        value = new ClassType(this.WebFormNode().Model, "SideLabel");                        
                        return true;
                    }
                    else
                    {
                        value = new ClassType(this.WebFormNode().Model, "TextBlock_LeftText");
                        return true;
                    }
                case "RightTextTheme":
                    if ((this.WebFormNode().RootNode as WebFormNode).Generator == WebFormGenerators_Enum.WebPanel)
                    {
                        value = new ClassType(this.WebFormNode().Model, "SideLabel");
                        return true;
                    }
                    else
                    {
                        value = new ClassType(this.WebFormNode().Model, "TextBlock_RightText");
                        return true;
                    }
                case "AlternateText":
                    {
                        value = null;
                        // The image test is made on the item's BasedOn reference, not on the
                        // item's own type. For a non-image item value stays null, so the method
                        // returns false.
                        SDTItem sdtItem = PropertyToSDTITem(properties);
                        if (sdtItem != null && IsImageVariable(sdtItem.BasedOn, this.WebFormNode().Model))
                        {
                            value = properties.GetPropertyValue<string>("Description");
                        }
                    }
                    return value != null;
                case "Readonly":
                    // Read-only is the default in every context.
                    value = true;
                    return true;
                case "AutoResize":
                    {                        
                        // With no BasedOn reference the default is true. Otherwise the value is
                        // copied from the AutoResize property of the domain or attribute it is
                        // based on.
                        BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                        if (basedOnRef == null)
                        {
                            value = true;
                            return true;
                        }
                        KBObject baseObj = this.WebFormNode().Model.Get(basedOnRef.ToObjectReference());
                        value = baseObj.GetPropertyValue<bool>("AutoResize");
                    }
                    return true;
                case "Description":
                    {
                        // Starts as an empty string, so a missing SDT, a missing FieldSpecifier or
                        // a null item all return false through the empty-string check at the end.
                        value = "";
                        SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
                        if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                        {
                            try
                            {
                                SDTItem sdtItem = (SDTItem)sdt.GetFromHierarchy(properties.GetPropertyValue<string>("FieldSpecifier"));
                                if (sdtItem != null)
                                {
                                    value = sdtItem.Description;
                                }
                            }
                            catch (System.Exception)
                            {
                                // A field path that fails to resolve reports no default with a
                                // null value and skips the empty-string check.
                                value = null;
                                return false;
                            }
                        }
                    }
                    return !string.IsNullOrEmpty((string)value);
                case "DescriptionTheme":
                    value = GetDefaultDescriptionThemeValue();
                    return true;                    
                case "FieldSpecifier":
                    {
                        // When the node is nested under an SDT level, the field is qualified with
                        // that level. For example, level "Items" and Field "Price" give
                        // "Items.Price", and with no level the result is just "Price".
                        string parentLevel = string.Empty;
                        GetParentSDTAndLevel(this, out parentLevel);
                        if (!string.IsNullOrEmpty(parentLevel))
                        {
                            value = string.Concat(parentLevel, ".", properties.GetPropertyValue<string>("Field"));
                        }
                        else
                        {
                            value = properties.GetPropertyValue<string>("Field");
                        }
                    }                       
                    return value != null;
                case "SDT":
                    // The SDT default is the one found by walking the parents. The level that
                    // GetParentSDTAndLevel also returns is discarded here.
                    value = GetParentSDTAndLevel(this, out _);
                    return value != null;
                case "DatePicker":
                    // The date picker is on unless the database setting is exactly "No", so a
                    // missing or null setting also enables it.
                    value = (GxContext.GetDataBaseSettings(this.WebFormNode()).GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No");
                    return true;
                case "ShowInExtraSmall":
                    // Only the first child of the parent is shown by default on extra-small
                    // screens.
                    value = this.GetParent().Children.First<BaseDesignerNode>() == this;
                    return true;
                case "ShowInSmall":
                    // The breakpoint defaults form a chain: Small mirrors Medium's value and
                    // Medium mirrors Large's.
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "Height":
                case "Width":
                    {
                        BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                        // Nodes directly under grid columns, matched here with "is" so subclasses
                        // count too, and nodes with no BasedOn reference get an empty size.
                        if (basedOnRef == null || this.GetParent() is GridColumnsNode)
                        {
                            value = "";
                            return true;
                        }
                        KBObject baseObj = this.WebFormNode().Model.Get(basedOnRef.ToObjectReference());
                        // Width maps to the based-on object's GxWidth property, and Height maps to
                        // its GxHeight property.
                        value = baseObj.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                        return true;
                    }
                case "RequiredSymbol":
                    {
                        // The required symbol and its theme come from the designer settings of the
                        // form part. A null setting means no default.
                        WebPanelDesignerSettings settings = ((FormDesignerPart)base.WebFormNode()).GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.RequiredSymbol;
                        return value != null;
                    }    
                case "RequiredSymbolTheme":
                    {
                        WebPanelDesignerSettings settings = ((FormDesignerPart)base.WebFormNode()).GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.RequiredSymbolTheme;
                        return value != null;
                    }                
                default:
                    // An unhandled property name is an error, reported with both the property name
                    // and this node's name.
                    throw new WebPanelDesignerException(string.Format(Messages.NoDefaultValue, propertyName, this.Name));
            }
        }

        // Resolves the SDT item from the SDT and FieldSpecifier values in the given bag. Returns
        // null when either is missing. Exceptions from GetFromHierarchy are not caught here, so
        // they reach the caller.
        private SDTItem PropertyToSDTITem(IPropertyBag properties)
        {
            SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
            if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
            {
                return (SDTItem)sdt.GetFromHierarchy(properties.GetPropertyValue<string>("FieldSpecifier"));
            }
            return null;
        }

        // Returns true only when the reference resolves to a Domain or an Attribute whose type is
        // BITMAP. A null reference or any other kind of object returns false.
        bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
        {
            if(basedOnRef != null)
            {
                KBObject baseObj = model.Get(basedOnRef.ToObjectReference());
                if (baseObj is Domain)
                {
                    if ((baseObj as Domain).Type == Jalnora.Genexus.Common.eDBType.BITMAP)
                    {
                        return true;
                    }
                }
                else if (baseObj is Attribute)
                {
                    if ((baseObj as Attribute).Type == Jalnora.Genexus.Common.eDBType.BITMAP)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
