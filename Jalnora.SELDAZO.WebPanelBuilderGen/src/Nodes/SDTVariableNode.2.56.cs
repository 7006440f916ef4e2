/*
 * Supplies default property values for an SDT variable node in the web panel designer, answering
 * one property name at a time through GetDefaultValue and a property bag. Defaults come from the
 * node's place in the tree (grid column, or attributes under a grid or multiple selection), from
 * designer settings, from the SDT item that FieldSpecifier points at, and from the object
 * referenced by BasedOn. Two private helpers find the SDT item in the bag and test whether a
 * referenced domain or attribute has image type; the AlternateText default uses both. A property
 * name with no case raises a designer exception instead of returning false.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.SubTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebForms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;
using System;
using System.Linq;
using Jalnora.SELDAZO.LanviRa;
using Jalnora.SELDAZO.GXLayout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.Common.Framework.Log;
using BasedOnReference = Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef and ControlDef name template substitutes the node's InternalName; for a
    // node named Customer, the variable control becomes "SDTVar_Customer" and the row selection
    // variable "S_Customer".
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(global::LanviRa.Resources.Icons),
        InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Temporal, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Temporal, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Temporal, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Temporal, "SelectionSummary_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Temporal, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Temporal, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Temporal, "TextBlock_var_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Temporal, "Table_Container_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Temporal, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Temporal, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Temporal, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Temporal, "RunTimeSelector_TextBlock_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        #region Methods

        #region INodeGetDefaultValue

        // A true result means value holds the default to use and false means none applies; several
        // branches return true even when value is an empty string.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Theme":
                    // Exact type comparison, so a subclass of GridColumnsNode does not take this
                    // branch, unlike the `is` checks used below.
                    if (GetParent().GetType() == typeof(GridColumnsNode))
                    {
                        // The item's type picks the class: an IMAGE item gets the image grid
                        // class, and every other type gets the plain grid class.
                        SDTItem gridItem = (SDTItem)GetSDTFromReference(SDT).FindPath(FieldSpecifier);
                        if (gridItem.Type == eDBType.IMAGE)
                            value = new ClassType(GetModel(), "Attribute_Image_Grid");
                        else
                            value = new ClassType(GetModel(), "Attribute_Grid");
                    }
                    else
                    {
                        AttributesNode attrnode = GetParent<AttributesNode>();
                        // Attributes placed under a grid or a multiple selection node use the box
                        // class; elsewhere GetDefaultThemeForItem chooses among the four given
                        // classes.
                        if (attrnode != null && (attrnode.GetParent() is BaseGridNode || attrnode.GetParent() is MultipleSelectionNode))
                            value = new ClassType(GetModel(), "Attribute_Box");
                        else
                            value = GetDefaultThemeForItem(GetModel(), "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
                    }
                    // Theme always reports a default, since every path above assigns a class.
                    return true;

                case "RightTextTheme":
                    // Only the GeneXus generator uses the shared SideLabel class for side text;
                    // every other generator gets the right-side text block class.
                    value = (GetWebFormGeneratorType() != WebFormGenerators_Enum.GeneXus) ?
                        new ClassType(GetModel(), "TextBlock_RightText") : new ClassType(GetModel(), "SideLabel");
                    return value != null;

                case "LeftTextTheme":
                    // Same rule as RightTextTheme, with the left-side class for non-GeneXus
                    // generators.
                    value = (GetWebFormGeneratorType() != WebFormGenerators_Enum.GeneXus) ?
                        new ClassType(GetModel(), "TextBlock_LeftText") : new ClassType(GetModel(), "SideLabel");
                    return value != null;

                case "DescriptionTheme":
                    value = GetDefaultDescriptionThemeValue();
                    return true;

                case "RequiredSymbolTheme":
                    // The default is read straight from the designer settings, so a null setting
                    // makes this return false.
                    WebPanelDesignerSettings designerSettings = GetSettingsProperties<WebPanelDesignerSettings>();
                    value = designerSettings.DefaultAsteriskThemeClass;
                    return value != null;

                case "ShowInSmall":
                    // Visibility defaults cascade down the breakpoints: ShowInSmall follows
                    // ShowInMedium, which follows ShowInLarge, so clearing Large also clears the
                    // smaller sizes that still use defaults.
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;

                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;

                case "ShowInExtraSmall":
                    // By default, only the first child of the parent is shown on extra-small
                    // screens.
                    value = (GetParent().Children.First() == this);
                    return true;

                case "Description":
                    // Starting from an empty string means a missing SDT or FieldSpecifier falls
                    // through to the IsNullOrEmpty check and returns false.
                    value = "";
                    SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
                    if (sdt != null)
                    {
                        if (properties.GetPropertyValue<string>("FieldSpecifier") != null)
                        {
                            try
                            {
                                SDTItem item = (SDTItem)sdt.FindPath(properties.GetPropertyValue<string>("FieldSpecifier"));
                                if (item != null)
                                    value = item.Description;
                            }
                            catch (System.Exception)
                            {
                                // A failing path lookup or cast reports no default instead of
                                // letting the exception reach the caller.
                                value = null;
                                return false;
                            }
                        }
                    }
                    // An item found with an empty description also yields false.
                    return (!String.IsNullOrEmpty((string)value));

                case "Width":
                case "Height":
                    BasedOnReference sizeReference = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    // Nodes without BasedOn and nodes inside grid columns get an empty size, which
                    // still counts as a default.
                    if (sizeReference == null || GetParent() is GridColumnsNode)
                    {
                        value = "";
                        return true;
                    }
                    KBObject sizeTarget = GetModel().Objects.Get(sizeReference.ObjectTypeGuid, sizeReference.ObjectId);
                    // Width reads GxWidth and Height reads GxHeight from the object that BasedOn
                    // references.
                    value = sizeTarget.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                    return true;

                case "SDT":
                    string sdtLevel;
                    // The SDT comes from walking the parent chain; the level found alongside it is
                    // not used here.
                    value = GetParentSDTAndLevel(this, out sdtLevel);
                    return value != null;

                case "FieldSpecifier":
                    string level = string.Empty;
                    GetParentSDTAndLevel(this, out level);
                    // The parent's level prefixes the field: level "Items" with Field "Price"
                    // gives "Items.Price", and no level gives just "Price".
                    if (!String.IsNullOrEmpty(level))
                        value = level + "." + properties.GetPropertyValue<string>("Field");
                    else
                        value = properties.GetPropertyValue<string>("Field");
                    return value != null;

                case "AlternateText":
                    value = null;
                    SDTItem imageItem = PropertyToSDTITem(properties);
                    // Alternate text defaults to the Description only for items based on an image
                    // domain or image attribute; otherwise it returns false.
                    if (imageItem != null && IsImageVariable((Jalnora.Genexus.Common.CustomTypes.BasedOnReference)BasedOnReference.Get(imageItem), GetModel()))
                        value = properties.GetPropertyValue<string>("Description");
                    return value != null;

                case "AutoResize":
                    BasedOnReference itemReference = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (itemReference != null)
                    {
                        KBObject target = GetModel().Objects.Get(itemReference.ObjectTypeGuid, itemReference.ObjectId);
                        // AutoResize is inherited from the BasedOn object, and it is true when
                        // there is no reference.
                        value = target.GetPropertyValue<bool>("AutoResize");
                    }
                    else
                        value = true;
                    return true;

                case "Readonly":
                    // SDT variables default to read-only.
                    value = true;
                    return true;

                case "RequiredSymbol":
                    WebPanelDesignerSettings designerSettings2 = GetSettingsProperties<WebPanelDesignerSettings>();
                    value = designerSettings2.ShowAsteriskInRequiredFields;
                    return value != null;

                default:
                    // Any property name not handled above throws, so a new property with a dynamic
                    // default needs its own case.
                    throw new Exception.WebPanelDesignerException("The dynamic filter of the '" + propertyName + "' property was not implemented in '" + this.GetType() + "'.");
            }
        }

        // Does the same lookup as the Description case, but without catching exceptions; returns
        // null when the SDT cannot be found or FieldSpecifier is absent.
        private SDTItem PropertyToSDTITem(IPropertyBag properties)
        {
            SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
            if (sdt != null)
            {
                if (properties.GetPropertyValue<string>("FieldSpecifier") != null)
                {
                    return (SDTItem)sdt.FindPath(properties.GetPropertyValue<string>("FieldSpecifier"));
                }
            }
            return null;
        }

        // Returns true only when the reference resolves to a Domain or an Attribute whose type is
        // IMAGE; a null reference or an unresolved object gives false.
        private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef == null)
            {
                return false;
            }
            KBObject target = model.Objects.Get(basedOnRef.ObjectTypeGuid, basedOnRef.ObjectId);
            if (target != null)
            {
                // The `as` casts let one resolved object be checked against both kinds without
                // throwing on a type that is neither.
                Domain domain = target as Domain;
                if (domain != null && domain.Type == eDBType.IMAGE)
                {
                    return true;
                }
                Jalnora.Genexus.Common.Objects.Attribute attribute = target as Jalnora.Genexus.Common.Objects.Attribute;
                if (attribute != null && attribute.Type == eDBType.IMAGE)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #endregion

    }

}
