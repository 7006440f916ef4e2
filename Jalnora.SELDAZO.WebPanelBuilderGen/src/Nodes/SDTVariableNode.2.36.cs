/*
 * Supplies default values for a form designer node's properties and resolves the SDT item the node
 * is bound to. GetDefaultValue switches on the property name. A case returns true when its default
 * should be used and false when it has none, and an unknown name throws. Many defaults are derived
 * from other entries in the same property bag (FieldSpecifier, ShowInLarge, BasedOn, Description),
 * so they can only be as good as those entries. Others come from the form's designer settings, the
 * parent node's type or the node's position among its siblings. PropertyToSDTITem and
 * IsImageVariable serve the AlternateText case.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Encoding;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.IO;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Core.Helpers;
using Artech.FrameworkConfiguration.Common.EncodingHandling;
using Artech.FrameworkConfiguration.Common.Languages;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Layouts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.Parts.Dynamic;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.UserControl;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Gen;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Types;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every control and variable name pattern below contains the {InternalName} placeholder, which
    // gives each node its own set of names, such as SDTVar_Customer for a node named Customer.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), CaptionProperties = "SDT:Field", InternalNameVisible = false, InternalNameDescription = "Name")]
    [ControlDef("ContextHelpImage", ControlType_Enum.ControlClass, ControlVisibilityType_Enum.SpecificString, "{InternalName}_var_ContextHelpImage")]
    [ControlDef("TableContainer", ControlType_Enum.ControlClass, ControlVisibilityType_Enum.SpecificString, "Table_Container_{InternalName}")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.ControlClass, ControlVisibilityType_Enum.SpecificString, "TextBlock_var_Required_{InternalName}")]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.ControlClass, ControlVisibilityType_Enum.SpecificString, "{InternalName}_ColumnsFilterSection")]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.ControlClass, ControlVisibilityType_Enum.SpecificString, "RunTimeSelector_TextBlock_{InternalName}")]
    [ControlDef("RightText", ControlType_Enum.ControlClass, ControlVisibilityType_Enum.SpecificString, "{InternalName}_var_RightText")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.SpecificString, "IsVisibleSDTVar_{InternalName}")]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.SpecificString, "S_{InternalName}")]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.SpecificString, "GridKey_{InternalName}")]
    [ControlDef("Label", ControlType_Enum.ControlClass, ControlVisibilityType_Enum.SpecificString, "TextBlock_var_{InternalName}")]
    [ControlDef("LeftText", ControlType_Enum.ControlClass, ControlVisibilityType_Enum.SpecificString, "{InternalName}_var_LeftText")]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.SpecificString, "SelectionSummary_{InternalName}")]
    [ControlDef("Variable", ControlType_Enum.ControlClass, ControlVisibilityType_Enum.SpecificString, "SDTVar_{InternalName}")]
    public partial class SDTVariableNode : BaseDesignerNode,
        INoSkip,
        IWebFormGenerator,
        INodeIsVisibleProperty,
        INodeGetDefaultValue,
        IVariablesGenerator,
        IGridSDTVariableNode,
        IGetAvailableConditionalColumnClasses
    {
        // Every case assigns value before returning, so callers can read it whenever true comes
        // back. A false return means value is null or empty and carries no default.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings settings;

            switch (propertyName)
            {
                case "Readonly":
                    // Readonly has no conditions and is always true by default.
                    value = true;
                    return true;

                case "AlternateText":
                    value = null;
                    // Alternate text is defaulted only for items whose BasedOn resolves to an
                    // image domain or attribute. It then reuses the Description property, so a
                    // null description still yields false.
                    SDTItem item = PropertyToSDTITem(properties);
                    if ((item != null) && IsImageVariable(item.BasedOn, KBObject.Model))
                    {
                        value = properties.GetPropertyValue<string>("Description");
                    }
                    return value != null;

                case "RequiredSymbol":
                    // The owning KBObject is cast to FormDesignerPart to reach the designer
                    // settings. A missing default symbol makes the case return false.
                    settings = ((FormDesignerPart)KBObject).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.DefaultRequiredSymbol;
                    return value != null;

                case "RequiredSymbolTheme":
                    settings = ((FormDesignerPart)KBObject).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.DefaultRequiredSymbolTheme;
                    return value != null;

                case "SDT":
                    string level;
                    // Only the parent SDT is wanted here, so the level returned alongside it is
                    // discarded.
                    value = GetParentSDTAndLevel(this, out level);
                    return value != null;

                case "FieldSpecifier":
                    string parentLevel = string.Empty;
                    // The field name is qualified with the parent level. For example, level
                    // "Items.Item" and Field "Code" give "Items.Item.Code". With a non-empty level
                    // the concatenation is never null, so this returns true even when Field is
                    // unset.
                    GetParentSDTAndLevel(this, out parentLevel);
                    if (!string.IsNullOrEmpty(parentLevel))
                    {
                        value = parentLevel + "." + properties.GetPropertyValue<string>("Field");
                    }
                    else
                    {
                        value = properties.GetPropertyValue<string>("Field");
                    }
                    return value != null;

                case "ShowInExtraSmall":
                    // Only the first child of the parent is shown on extra-small screens by
                    // default.
                    value = Parent.Children.First() == this;
                    return true;

                case "ShowInSmall":
                    // ShowInSmall follows ShowInMedium, which in turn follows ShowInLarge.
                    // Changing ShowInLarge therefore cascades down to any smaller size still left
                    // at its default.
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;

                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;

                case "Description":
                    // The default starts empty, so a missing SDT, a missing FieldSpecifier or an
                    // unknown item all end in a false return.
                    value = string.Empty;
                    SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
                    if ((sdt != null) && (properties.GetPropertyValue<string>("FieldSpecifier") != null))
                    {
                        try
                        {
                            SDTItem descriptionItem = sdt.GetItemByQualifiedName(properties.GetPropertyValue<string>("FieldSpecifier"));
                            if (descriptionItem != null)
                            {
                                value = descriptionItem.Description;
                            }
                        }
                        catch (System.Exception)
                        {
                            // Any exception from the qualified-name lookup is swallowed. It is
                            // reported as "no default" rather than propagated.
                            value = null;
                            return false;
                        }
                    }
                    return !string.IsNullOrEmpty((string)value);

                case "LeftTextTheme":
                    // WebComponent forms use the SideLabel class for side texts. All other
                    // generator types use the dedicated left-text class.
                    if ((((FormDesignerPart)KBObject).Tree as WebFormNode).WebFormGeneratorType != WebFormGenerators_Enum.WebComponent)
                    {
                        value = new ClassType(KBObject.Model, "TextBlock_LeftText");
                    }
                    else
                    {
                        value = new ClassType(KBObject.Model, "SideLabel");
                    }
                    return value != null;

                case "RightTextTheme":
                    // Mirrors LeftTextTheme: SideLabel for WebComponent forms, otherwise the
                    // right-text class.
                    if ((((FormDesignerPart)KBObject).Tree as WebFormNode).WebFormGeneratorType != WebFormGenerators_Enum.WebComponent)
                    {
                        value = new ClassType(KBObject.Model, "TextBlock_RightText");
                    }
                    else
                    {
                        value = new ClassType(KBObject.Model, "SideLabel");
                    }
                    return value != null;

                case "AutoResize":
                    // Without a BasedOn reference the node resizes automatically. Otherwise it
                    // copies the AutoResize flag of the referenced object, which is read through
                    // PropertiesObject.
                    if (properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") == null)
                    {
                        value = true;
                        return true;
                    }
                    Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference autoResizeBasedOn = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
                    KBObject autoResizeObject = KBObject.Model.Get(autoResizeBasedOn);
                    value = ((PropertiesObject)autoResizeObject).GetPropertyValue<bool>("AutoResize");
                    return true;

                case "Theme":
                    // This is an exact type test, so a node whose parent derives from
                    // GridColumnsNode falls through to the later checks. The item is looked up
                    // from the node's own SDT and FieldSpecifier rather than from the property
                    // bag.
                    if (Parent.GetType() == typeof(GridColumnsNode))
                    {
                        SDTItem gridItem = GetSDTFromReference(SDT).GetItemByQualifiedName(FieldSpecifier);
                        // Image items in a grid column get the image grid class. Any other item,
                        // including one not found, gets the plain grid class.
                        if ((gridItem != null) && (gridItem.Type == eDBType.IMAGE))
                        {
                            value = new ClassType(KBObject.Model, "Attribute_Image_Grid");
                        }
                        else
                        {
                            value = new ClassType(KBObject.Model, "Attribute_Grid");
                        }
                        return true;
                    }
                    // The nearest AttributesNode ancestor decides the box style. It applies only
                    // when that ancestor sits directly under a grid or a multiple selection node.
                    AttributesNode attributesNode = base.GetParent<AttributesNode>();
                    if ((attributesNode != null) && ((attributesNode.Parent is BaseGridNode) || (attributesNode.Parent is MultipleSelectionNode)))
                    {
                        value = new ClassType(KBObject.Model, "Attribute_Box");
                        return true;
                    }
                    // Outside grids the choice is left to GetDefaultThemeForItem, with four
                    // candidate classes for it to pick from.
                    value = GetDefaultThemeForItem(KBObject.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
                    return true;

                case "DescriptionTheme":
                    value = GetDefaultDescriptionThemeValue();
                    return true;

                case "Height":
                case "Width":
                    // Unlike the Theme case, this uses an is test, so a parent derived from
                    // GridColumnsNode also gets an empty size.
                    if ((properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") == null) || (this.Parent is GridColumnsNode))
                    {
                        value = string.Empty;
                        return true;
                    }
                    Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference sizeBasedOn = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
                    KBObject sizeObject = KBObject.Model.Get(sizeBasedOn);
                    // One case serves both properties. Width reads GxWidth and Height reads
                    // GxHeight from the based-on object.
                    value = ((PropertiesObject)sizeObject).GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
                    return true;

                default:
                    // An unhandled property name is an error. The message includes the name and
                    // this node's GUID.
                    throw new WebPanelDesignerException(string.Format(Messages.ARG_PROPERTY_NOT_FOUND, propertyName, GUID));
            }
        }

        // Returns null when the SDT reference does not resolve or FieldSpecifier is unset. Unlike
        // the Description case, exceptions from GetItemByQualifiedName are not caught here and
        // reach the caller.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private SDTItem PropertyToSDTITem(IPropertyBag properties)
        {
            SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
            if (sdt != null)
            {
                if (properties.GetPropertyValue<string>("FieldSpecifier") != null)
                {
                    return sdt.GetItemByQualifiedName(properties.GetPropertyValue<string>("FieldSpecifier"));
                }
            }
            return null;
        }

        // Takes the Genexus custom-types BasedOnReference, which is a different type from the
        // ObjectDesigner one that the AutoResize and size cases read.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
        {
            if (basedOnRef != null)
            {
                // A null reference or an object that does not resolve yields false.
                KBObject obj = model.Get(basedOnRef);
                if (obj != null)
                {
                    // Only a Domain or an Attribute with DBType IMAGE counts as an image. Any
                    // other kind of object returns false.
                    if ((obj is Domain) && (((Domain)obj).DBType == eDBType.IMAGE)) return true;
                    if ((obj is Jalnora.Genexus.Common.Objects.Attribute) && (((Jalnora.Genexus.Common.Objects.Attribute)obj).DBType == eDBType.IMAGE)) return true;
                }
            }
            return false;
        }
    }
}
