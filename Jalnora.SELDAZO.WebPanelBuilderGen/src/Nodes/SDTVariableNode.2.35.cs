/*
 * Supplies the default value of each property of an SDT-variable node in the web panel designer.
 * GetDefaultValue dispatches on the property name and draws the default from one of several
 * sources: the designer settings of the owning form part, the object named by the node's BasedOn
 * reference, the SDT item found through the SDT reference and field specifier, the node's position
 * in the node tree, or another property in the same bag. PropertyToSDTITem and IsImageVariable
 * back the AlternateText case. The boolean result tells the caller whether a default was produced,
 * and an unhandled name raises WebPanelDesignerException.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Definition;
using Artech.Common.Framework.Diagnostics;
using Artech.Common.Framework.Interaction;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Info;
using Artech.Udm.Framework.Models;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Windows.Forms;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Designer node for an SDT variable; the attributes declare the generated controls and
    // variables, each named from a template filled with the node's InternalName, for example
    // "SDTVar_{InternalName}" for the variable control.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("ContextHelpImage", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.NormalAndUser, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.NormalAndUser, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.NormalAndUser, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.NormalAndUser, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.NormalAndUser, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.NormalAndUser, "{InternalName}_var_RightText", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.NormalAndUser, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NormalAndUser, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.NormalAndUser, "GridKey_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.NormalAndUser, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.NormalAndUser, "{InternalName}_var_LeftText", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NormalAndUser, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.NormalAndUser, "SDTVar_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // Returns true when value holds a usable default and false when it does not; each case
        // below either returns or assigns and returns, so control reaches the throw at the end
        // only for a name no case handles.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "RequiredSymbol":
                    // Part must be a FormDesignerPart or the cast throws; a null symbol in the
                    // settings makes this return false.
                    value = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().RequiredSymbol;
                    return value != null;

                case "SDT":
                    {
                        string parentSDTName;
                        // The returned parent SDT reference is the default; the out name is not
                        // used in this case.
                        value = GetParentSDTAndLevel(this, out parentSDTName);
                        return value != null;
                    }

                case "Height":
                case "Width":
                    // An empty size is used when nothing is BasedOn or when the parent is a
                    // GridColumnsNode (or a subclass, since this uses "is"); otherwise the size
                    // comes from the based-on object.
                    if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || this.GetParent() is GridColumnsNode)
                    {
                        value = "";
                        return true;
                    }
                    else
                    {
                        BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                        KBObject basedOn = this.Part.Model.GetObject(basedOnRef.GetDefinition());
                        // Maps the requested name to the KB property, so "Width" reads "GxWidth"
                        // and "Height" reads "GxHeight".
                        value = basedOn.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                        return true;
                    }

                case "FieldSpecifier":
                    {
                        string parentSDTName = string.Empty;
                        GetParentSDTAndLevel(this, out parentSDTName);
                        // Without a parent SDT the field name stands alone; with one it is
                        // qualified, so parent "Customer" and Field "Name" give "Customer.Name".
                        if (String.IsNullOrEmpty(parentSDTName))
                        {
                            value = properties.GetPropertyValue<string>("Field");
                        }
                        else
                        {
                            value = parentSDTName + "." + properties.GetPropertyValue<string>("Field");
                        }
                        // With a parent name the concatenation is never null, even when Field is
                        // null, so only the unqualified path can return false here.
                        return value != null;
                    }

                case "RequiredSymbolTheme":
                    value = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().RequiredSymbolTheme;
                    return value != null;

                case "DescriptionTheme":
                    value = GetDefaultDescriptionThemeValue();
                    return true;

                case "Theme":
                    // An exact type match, so a subclass of GridColumnsNode falls to the else
                    // branch; the item is looked up through this node's own SDT and FieldSpecifier
                    // rather than the property bag.
                    if (this.GetParent().GetType() == typeof(GridColumnsNode))
                    {
                        SDTItem m = (SDTItem)GetSDTFromReference(SDT).GetItem(FieldSpecifier);
                        // Bitmap items in grid columns get the image grid class, every other item
                        // the plain grid class.
                        if (m != null && m.Type == eDBType.BITMAP)
                            value = new ClassType(this.Part.Model, "Attribute_Image_Grid");
                        else
                            value = new ClassType(this.Part.Model, "Attribute_Grid");
                        return true;
                    }
                    else
                    {
                        var attributesNode = this.GetParent<AttributesNode>();
                        // Variables inside an AttributesNode that belongs to a grid or a
                        // multiple-selection node use the box class instead of the
                        // transaction-style classes.
                        if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
                        {
                            value = new ClassType(this.Part.Model, "Attribute_Box");
                            return true;
                        }
                        value = GetDefaultThemeForItem(this.Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
                        return true;
                    }

                case "Description":
                    {
                        value = "";
                        // Starts from an empty string, so a missing SDT, missing field specifier
                        // or missing item all end in a false result below.
                        Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
                        if (sdt != null)
                        {
                            string fieldSpecifier = properties.GetPropertyValue<string>("FieldSpecifier");
                            if (fieldSpecifier != null)
                            {
                                try
                                {
                                    SDTItem i = (SDTItem)sdt.GetItem(fieldSpecifier);
                                    if (i != null)
                                        value = i.Description;
                                }
                                catch (System.Exception)
                                {
                                    // Any failure while resolving the item is reported as no
                                    // default rather than propagated.
                                    value = null;
                                    return false;
                                }
                            }
                        }
                        // True only when the SDT item gave a non-empty description.
                        return !string.IsNullOrEmpty((string)value);
                    }

                case "LeftTextTheme":
                    // For the GeneXusSD component type the left text uses the SideLabel class;
                    // other types use the left-text class. A new ClassType is assigned either way,
                    // so the null check yields true.
                    if ((((FormDesignerPart)this.Part).RootNode as WebFormNode).ComponentType != WebFormGenerators_Enum.GeneXusSD)
                        value = new ClassType(this.Part.Model, "TextBlock_LeftText");
                    else
                        value = new ClassType(this.Part.Model, "SideLabel");
                    return value != null;

                case "RightTextTheme":
                    if ((((FormDesignerPart)this.Part).RootNode as WebFormNode).ComponentType != WebFormGenerators_Enum.GeneXusSD)
                        value = new ClassType(this.Part.Model, "TextBlock_RightText");
                    else
                        value = new ClassType(this.Part.Model, "SideLabel");
                    return value != null;

                case "ShowInMedium":
                    // Medium visibility defaults to whatever the bag returns for ShowInLarge, and
                    // ShowInSmall below defaults from ShowInMedium, so a value set at a larger
                    // size carries down to the smaller ones.
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;

                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;

                case "ShowInExtraSmall":
                    // True only when this node is the first child of its parent; the object casts
                    // force a reference comparison.
                    value = (object)((IEnumerable<BaseDesignerNode>)this.GetParent().Children).First() == (object)this;
                    return true;

                case "AutoResize":
                    // Without a BasedOn reference auto-resize defaults to true; otherwise it
                    // copies the based-on object's AutoResize value.
                    if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null)
                    {
                        value = true;
                        return true;
                    }
                    else
                    {
                        BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                        KBObject basedOn = this.Part.Model.GetObject(basedOnRef.GetDefinition());
                        value = basedOn.GetPropertyValue<bool>("AutoResize");
                        return true;
                    }

                case "Readonly":
                    value = true;
                    return true;

                case "AlternateText":
                    {
                        // Alternate text is defaulted only for image items: a missing item or a
                        // non-image BasedOn leaves value null and returns false.
                        value = null;
                        SDTItem var = PropertyToSDTITem(properties);
                        if (var == null)
                            return value != null;
                        if (!IsImageVariable(var.BasedOn, this.Part.Model))
                            return value != null;
                        // For image items the alternate text reuses the Description property,
                        // whose own default comes from the SDT item.
                        value = properties.GetPropertyValue<string>("Description");
                        return value != null;
                    }
            }
            // Includes the node's fully qualified name so the failing node can be identified.
            throw new WebPanelDesignerException(string.Format("Could not find node {0} for node {1}", propertyName, this.FullyQualifiedName));
        }

        // Resolves the SDT item named by the bag's SDT reference and FieldSpecifier; returns null
        // when the SDT cannot be resolved or no specifier is set, and unlike the Description case
        // it does not catch failures from GetItem.
        private SDTItem PropertyToSDTITem(IPropertyBag properties)
        {
            Jalnora.Genexus.Common.Objects.SDT SDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
            if (SDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
            {
                return (SDTItem)SDT.GetItem(properties.GetPropertyValue<string>("FieldSpecifier"));
            }
            return null;
        }

        // True only when the reference resolves to a Domain or an Attribute of type BITMAP; a null
        // reference, an unresolved object or any other kind of object gives false.
        private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
        {
            KBObject basedOn = null;
            if (basedOnRef != null)
            {
                basedOn = model.GetObject(basedOnRef.GetDefinition());
                if (basedOn != null)
                {
                    if (basedOn is Domain && (basedOn as Domain).Type == eDBType.BITMAP)
                        return true;
                    if (basedOn is Jalnora.Genexus.Common.Objects.Attribute && (basedOn as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.BITMAP)
                        return true;
                }
            }
            return false;
        }
    }
}
