/*
 * Supplies default values for the properties of an SDT variable node in the web panel designer,
 * picking a case by property name in one switch. Defaults come from the designer settings of the
 * Part, the knowledge base design model properties, the referenced SDT and the item at its field
 * path, the BasedOn object, or the node's place among its siblings and ancestors. Several cases
 * read other properties of the same bag, so responsive visibility cascades from larger to smaller
 * sizes and FieldSpecifier is built from Field. The boolean result says whether a usable default
 * was produced, and a property name with no case throws instead of returning.
 */
using System;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Validations;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.UI.Framework.Options;
using Artech.Architecture.UI.Framework.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Artech.Architecture.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.ObjectPropertyProviders;
using Jalnora.SELDAZO.ObjectDesigner.Dependencies;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.Structure;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Globalization;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.AdaptiveForm;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Globalization.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Validation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Conditional;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Exceptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each icon, control, variable and method definition below pairs a key with a name template
    // built around {InternalName}.
    [IconDefAttribute("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
    [IconDefAttribute("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
    [IconDefAttribute("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
    [IconDefAttribute("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons)), IconDefAttribute("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
    [ControlDefAttribute("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleGenerator, "Table_Container_{InternalName}", true)]
    [ControlDefAttribute("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleGenerator, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDefAttribute("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleGenerator, "TextBlock_var_{InternalName}", true)]
    [ControlDefAttribute("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleGenerator, "{InternalName}_var_LeftText", true)]
    [ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleGenerator, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDefAttribute("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleGenerator, "{InternalName}_var_RightText", true)]
    [ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleGenerator, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDefAttribute("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleGenerator, "{InternalName}_GridSettingsContainer", true)]
    [ControlDefAttribute("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleGenerator, "SDTVar_{InternalName}", true)]
    [ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleGenerator, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.VisibleGenerator, "GridKey_{InternalName}", true)]
    [VariableDefAttribute("Iterator", VariableVisibilityType_Enum.VisibleGenerator, "{InternalName}_Iterator", true)]
    [VariableDefAttribute("MatchCount", VariableVisibilityType_Enum.VisibleGenerator, "{InternalName}_MatchCount", true)]
    [VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.VisibleGenerator, "SelectionSummary_{InternalName}", true)]
    [VariableDefAttribute("K2BDynamicComboValues", VariableVisibilityType_Enum.VisibleGenerator, "{InternalName}_DynamicComboValues", true)]
    [VariableDefAttribute("K2BDynamicComboValue", VariableVisibilityType_Enum.VisibleGenerator, "{InternalName}_DynamicComboValue", true)]
    [VariableDefAttribute("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.VisibleGenerator, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.VisibleGenerator, "S_{InternalName}", true)]
    [VariableDefAttribute("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.VisibleGenerator, "{InternalName}_SourceDPItem", true)]
    [MethodDefAttribute("LanviRaDynamicComboSetValues", MethodType_Enum.Internal, MethodVisibilityType_Enum.VisibleGenerator, "'{InternalName}_SetValues'", true)]
    [MethodDefAttribute("LanviRaDynamicComboCreateItem", MethodType_Enum.External, MethodVisibilityType_Enum.VisibleGenerator, "&{InternalName}.CreateItem", true)]
    [NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT",
            typeof(LanviRa.Resources.Icons), CaptionProperties = "SDT:Field",
            ImageProperties = "ElementRelativePosition:Visible:Required",
            InternalNameVisible = false, InternalNameDescription = "Name")]
    [VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.VisibleGenerator, "IsVisibleSDTVar_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator,
        INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses,
        ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        // Returns true when value holds a usable default and false when the source had nothing.
        // Every case assigns value before returning, so callers may read it even on false. Names
        // not listed in the switch fall through to the exception at the end rather than returning
        // false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "RequiredSymbol":
                    {
                        // The required symbol comes from the designer-wide settings of the Part,
                        // not from the node, so a null setting yields false.
                        WebPanelDesignerSettings webPanelDesignerSettings = Part.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = webPanelDesignerSettings.RequiredSymbolDefault;
                        return value != null;
                    }
                case "Description":
                    {
                        // Starting with an empty string means a missing SDT or a null
                        // FieldSpecifier ends at the IsNullOrEmpty check and returns false.
                        value = "";
                        SDT variableSDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
                        if (variableSDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                        {
                            // Any failure while resolving the path, including the cast below when
                            // the path names something other than an SDTItem, turns into a null
                            // value and false instead of propagating.
                            try
                            {
                                SDTItem sdtItem = (SDTItem)variableSDT.SDTItemFromPath(properties.GetPropertyValue<string>("FieldSpecifier"));
                                if (sdtItem != null)
                                {
                                    value = sdtItem.Description;
                                }
                            }
                            catch (System.Exception)
                            {
                                value = null;
                                return false;
                            }
                        }
                        // An item whose description is empty counts as no default, the same as an
                        // unresolved item.
                        return !string.IsNullOrEmpty((string)value);
                    }
                case "SDT":
                    {
                        string sdtName;
                        // Only the returned SDT reference is used here; the out name is discarded.
                        value = GetParentSDTAndLevel(this, out sdtName);
                        return value != null;
                    }
                case "FieldSpecifier":
                    {
                        string sdtName;
                        // Here only the out name matters. For example, sdtName "Items" and Field
                        // "Code" give "Items.Code", while an empty sdtName gives "Code" unchanged.
                        // False comes back only when there is no sdtName and Field is null.
                        GetParentSDTAndLevel(this, out sdtName);
                        if (!string.IsNullOrEmpty(sdtName))
                        {
                            value = sdtName + "." + properties.GetPropertyValue<string>("Field");
                        }
                        else
                        {
                            value = properties.GetPropertyValue<string>("Field");
                        }
                        return value != null;
                    }
                case "Theme":
                    {
                        // An exact type comparison, so a subclass of GridColumnsNode as parent
                        // does not take this branch. This branch reads the node's own SDT and
                        // FieldSpecifier properties rather than the bag passed in.
                        if (Parent.GetType() == typeof(GridColumnsNode))
                        {
                            SDTItem attproperties = (SDTItem)GetSDTFromReference(SDT).SDTItemFromPath(FieldSpecifier);
                            // Bitmap items in a grid column get the image grid class; every other
                            // item, or an unresolved one, gets the plain grid class.
                            if (attproperties != null && attproperties.EDType == eDBType.BITMAP)
                            {
                                value = new ClassType(KnowledgeBase, "Attribute_Image_Grid");
                                return true;
                            }
                            value = new ClassType(KnowledgeBase, "Attribute_Grid");
                            return true;
                        }
                        AttributesNode parent = this.GetParent<AttributesNode>();
                        // An attributes container whose parent is a grid or a multiple selection
                        // node gives its SDT items the box class.
                        if (parent != null && (parent.Parent is BaseGridNode || parent.Parent is MultipleSelectionNode))
                        {
                            value = new ClassType(KnowledgeBase, "Attribute_Box");
                            return true;
                        }
                        // Otherwise the class depends on the item, choosing among the plain, date,
                        // date-time and check box classes passed here.
                        value = GetDefaultThemeForItem(KnowledgeBase, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
                        return true;
                    }
                case "DescriptionTheme":
                    {
                        value = GetDefaultDescriptionThemeValue();
                        return true;
                    }
                case "LeftTextTheme":
                    {
                        // When the form part is not a WebFormNode, or uses another generator, the
                        // side label class is used.
                        WebFormNode webFormNode = FormDesignerPart as WebFormNode;
                        if (webFormNode != null && webFormNode.WebFormGeneration == WebFormGenerators_Enum.Artech)
                        {
                            value = new ClassType(KnowledgeBase, "TextBlock_LeftText");
                            return true;
                        }
                        value = new ClassType(KnowledgeBase, "SideLabel");
                        return true;
                    }

                case "RightTextTheme":
                    {
                        // Same choice as LeftTextTheme, with the right-text class for the Artech
                        // generator.
                        WebFormNode webFormNode = FormDesignerPart as WebFormNode;
                        if (webFormNode != null && webFormNode.WebFormGeneration == WebFormGenerators_Enum.Artech)
                        {
                            value = new ClassType(KnowledgeBase, "TextBlock_RightText");
                            return true;
                        }
                        value = new ClassType(KnowledgeBase, "SideLabel");
                        return true;
                    }

                case "RequiredSymbolTheme":
                    {
                        // Like RequiredSymbol, taken from the designer settings, so a null setting
                        // yields false.
                        WebPanelDesignerSettings webPanelDesignerSettings = Part.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = webPanelDesignerSettings.RequiredSymbolThemeDefault;
                        return value != null;
                    }

                case "DatePicker":
                    {
                        // Any value other than exactly "No", null included, turns the date picker
                        // on.
                        if (KnowledgeBase.DesignModelProperties.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No")
                        {
                            value = true;
                        }
                        else
                        {
                            value = false;
                        }
                        return true;
                    }
                    
                case "ShowInMedium":
                    {
                        // Each smaller screen size defaults to the value of the next larger one,
                        // so an unset ShowInSmall follows ShowInMedium, which follows ShowInLarge.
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
                        // By default only the first child of the parent is shown on extra small
                        // screens; every later sibling gets false.
                        value = Parent.Nodes.Cast<BaseDesignerNode>().First() == this;
                        return true;
                    }
                case "Width":
                case "Height":
                    {
                        // Width and Height come from the BasedOn object's GxWidth or GxHeight,
                        // except under a grid column node, where they default to an empty string.
                        // The result is true either way.
                        if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && !(Parent is GridColumnsNode))
                        {
                            var attribute = KnowledgeBase.GetObject(Types.Util.BasedOnToKBObjReference(properties.GetPropertyValue<BasedOnReference>("BasedOn"))) as KBObject;
                            value = attribute.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                        }
                        else
                        {
                            value = "";
                        }
                        return true;
                    }
                case "AutoResize":
                    {
                        // Without a BasedOn reference the node resizes automatically; with one, it
                        // copies the object's AutoResize setting.
                        if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null)
                        {
                            value = true;
                            return true;
                        }
                        var attribute = KnowledgeBase.GetObject(Types.Util.BasedOnToKBObjReference(properties.GetPropertyValue<BasedOnReference>("BasedOn"))) as KBObject;
                        value = attribute.GetPropertyValue<bool>("AutoResize");
                        return true;
                    }
                case "AlternateText":
                    {
                        value = null;
                        // Alternate text defaults to the description only for items whose based-on
                        // type is an image; any other item, or no item, leaves null and returns
                        // false.
                        SDTItem sdtItem = PropertyToSDTITem(properties);
                        if (sdtItem != null && IsImageVariable((Jalnora.Genexus.Common.CustomTypes.BasedOnReference)sdtItem.ItemBasedOn, KnowledgeBase))
                        {
                            value = properties.GetPropertyValue<string>("Description");
                        }
                        return value != null;
                    }
                case "Readonly":
                    {
                        // Readonly always defaults to true, whatever is in the bag.
                        value = true;
                        return true;
                    }
            }

            // Reached only by a property name with no case above; the message carries both the
            // property name and this node's name.
            throw new WebPanelDesignerException(string.Format(Messages.MissingDefaultValueForProperty, propertyName, this.Name));
        }
    }
}
